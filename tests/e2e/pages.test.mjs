import { test, after } from 'node:test';
import assert from 'node:assert/strict';
import { openPage, closeBrowser, solve, truthOutputs, isHidden } from './helpers.mjs';

after(closeBrowser);

const conversions = [
    ['/expression_to_logic_circuit', 'Boolean Expression To Logic Circuit', '#logicgateContainer', ['#stepContainer', '#truthtableContainer', '#kmapContainer']],
    ['/expression_to_simplified', 'Boolean Expression To Simplified', '#stepContainer', ['#truthtableContainer', '#kmapContainer', '#logicgateContainer']],
    ['/expression_to_kmap', 'Boolean Expression To KMap', '#kmapContainer', ['#stepContainer', '#truthtableContainer', '#logicgateContainer']],
    ['/expression_to_truth_table', 'Boolean Expression To Truth Table', '#truthtableContainer', ['#stepContainer', '#kmapContainer', '#logicgateContainer']],
];

test('each expression conversion route shows its own result first and the others behind the button', async () => {
    for (const [route, title, primary, others] of conversions) {
        const page = await openPage(route);
        await solve(page, 'A\\overline{B}+AB');
        assert.equal(await page.textContent('#title'), title);
        assert.equal(await isHidden(page, primary), false, route);
        for (const other of others) assert.equal(await isHidden(page, other), true, route + ' ' + other);

        await page.click('#allConvertBtn');
        for (const other of others) assert.equal(await isHidden(page, other), false, route + ' ' + other);
        assert.equal(await truthOutputs(page), 'FFTT');
        assert.deepEqual(page.errors, []);
    }
});

test('the learn pages typeset every formula, switch by their tabs and show the images', async () => {
    const page = await openPage('/learn');
    await page.waitForSelector('.learningpage .step-data[data-typeset]', { timeout: 60000 });
    for (const [tab, path, heading] of [['Truth Table', '/learn/truth_table', 'Truth Table'], ['K-Map', '/learn/kmap', 'K-Map'], ['Boolean Algebra', '/learn', 'Laws of Boolean Algebra']]) {
        await page.click('.topnav >> text=' + tab);
        await page.waitForURL('**' + path);
        await page.waitForFunction(() => document.querySelectorAll('.step-data').length > 0
            && document.querySelectorAll('.step-data:not([data-typeset])').length === 0);
        assert.equal(await page.textContent('.learningpage h1'), heading);
        const images = await page.$$eval('.learningpage img', imgs => imgs.map(img => img.complete && img.naturalWidth > 0));
        assert.ok(images.every(Boolean));
    }

    const laws = await openPage('/learning');
    await laws.waitForSelector('.step-data[data-typeset]', { timeout: 60000 });
    assert.equal(await laws.locator('.step-data:not([data-typeset])').count(), 0);
    assert.deepEqual(page.errors.concat(laws.errors), []);
});
