import { test, after } from 'node:test';
import assert from 'node:assert/strict';
import { openPage, closeBrowser, editorReady, solve, mathText, truthOutputs, isHidden } from './helpers.mjs';

after(closeBrowser);

test('Enter solves a typed expression: steps, answer, truth table, POS steps and both gate views', async () => {
    const page = await openPage('/');
    await editorReady(page);
    await page.click('#question');
    await page.keyboard.type('AB+A');
    await page.keyboard.press('!');
    await page.keyboard.type('B');
    await page.keyboard.press('ArrowRight');
    await page.keyboard.type('+C');
    await page.keyboard.press('Enter');
    await page.waitForSelector('#stepList .step');

    const headers = (await page.locator('#stepList .step-header').allTextContents()).map(h => h.split(':')[0]);
    assert.deepEqual(headers, ['Start', 'Apply the Distributive Law', 'Apply the Complement Law', 'Apply the Identity Law']);
    assert.deepEqual(await mathText(page, '#stepList .step > .step-data'), ['AB+AB―+C', 'A(B+B―)+C', 'A1+C', 'A+C']);
    assert.deepEqual(await mathText(page, '#answerLocation .step-data'), ['A+C']);
    assert.equal(await truthOutputs(page), 'FTFTTTTT');

    assert.equal(await isHidden(page, '#posStepList'), true);
    await page.click('#allConvertBtn');
    assert.equal(await isHidden(page, '#posStepList'), false);
    const pos = await mathText(page, '#posStepList .step > .step-data');
    assert.ok(pos.length > 2);
    assert.equal(pos.at(-1), 'A+C');

    assert.equal(await isHidden(page, '#minimalView'), false);
    assert.equal(await isHidden(page, '#originalView'), true);
    await page.click('text=View Non-minimalized');
    assert.equal(await isHidden(page, '#minimalView'), true);
    assert.equal(await isHidden(page, '#originalView'), false);
    assert.deepEqual(page.errors, []);
});

test('pointing at a step header token highlights the matching parts', async () => {
    const page = await openPage('/');
    await solve(page, '\\overline{A+B}+AB');

    await page.hover('#stepList .step:nth-child(2) .step-head');
    assert.ok(await page.locator('#stepList .highlight').count() > 0);
    await page.mouse.move(0, 0);
    assert.equal(await page.locator('#stepList .highlight').count(), 0);
});

test('brackets and negated groups typed in the editor reach the solver', async () => {
    const page = await openPage('/');
    await editorReady(page);
    await page.click('#question');
    await page.keyboard.type('(A+B');
    await page.keyboard.press('ArrowRight');
    await page.keyboard.type('C');
    await page.keyboard.press('Enter');
    await page.waitForSelector('#stepList .step');
    assert.deepEqual(await mathText(page, '#answerLocation .step-data'), ['CA+CB']);

    await page.evaluate(() => JsFunc.SetInputText(''));
    await page.click('#question');
    await page.keyboard.type('A+B');
    await page.keyboard.press('Shift+Home');
    await page.keyboard.press('!');
    assert.equal(await page.evaluate(() => JsFunc.GetQuestion()), '\\overline{A+B}');
    await page.keyboard.press('Enter');
    await page.waitForFunction(() => document.querySelectorAll('#stepList .step').length === 2);
    assert.deepEqual(await mathText(page, '#answerLocation .step-data'), ['A―B―']);
});

test('Go on an empty editor leaves the page as it was', async () => {
    const page = await openPage('/');
    await editorReady(page);
    await page.click('#submit-btn');
    assert.equal(await page.locator('#stepList .step').count(), 0);

    await solve(page, 'A+0');
    const before = await page.innerHTML('#stepList');
    await page.evaluate(() => JsFunc.SetInputText(''));
    await page.click('#submit-btn');
    assert.equal(await page.innerHTML('#stepList'), before);
    assert.deepEqual(page.errors, []);
});
