import { test, after } from 'node:test';
import assert from 'node:assert/strict';
import { openPage, closeBrowser, solve } from './helpers.mjs';

after(closeBrowser);

// The canvas title is the term of the group under the pointer.
async function groupAt(page, selector, x, y) {
    await page.locator(selector).scrollIntoViewIfNeeded();
    const box = await page.locator(selector).boundingBox();
    await page.mouse.move(box.x + 60 + (x - 0.5) * 50, box.y + 50 + (y - 0.5) * 50);
    return page.$eval(selector, canvas => canvas.title);
}

async function gates(page, selector) {
    return page.$$eval(selector + ' .gate', gs => gs.map(g => g.getAttribute('class').replace('gate gate-', '')
        + (g.querySelector('text') && g.getAttribute('class') === 'gate gate-input' ? ':' + g.textContent : '')));
}

test('the K-map and both gate diagrams are drawn from the solution', async () => {
    const page = await openPage('/');
    await solve(page, 'AB+A\\overline{B}+C');

    // Rows AB (00, 01, 11, 10), columns C (0, 1): A covers rows 3-4, C column 2, which wraps nothing.
    assert.equal(await groupAt(page, '#kmapCanvas', 1, 3), 'A');
    assert.equal(await groupAt(page, '#kmapCanvas', 1, 4), 'A');
    assert.equal(await groupAt(page, '#kmapCanvas', 2, 1), 'C');
    assert.equal(await groupAt(page, '#kmapCanvas', 1, 1), '');

    assert.deepEqual(await gates(page, '#minimalView'), ['output', 'or', 'input:A', 'input:C']);
    assert.deepEqual((await gates(page, '#originalView')).sort(),
        ['and', 'and', 'input:A', 'input:A', 'input:B', 'input:B', 'input:C', 'not', 'or', 'or', 'output']);
    assert.deepEqual(page.errors, []);
});

test('a group that wraps round the edges covers the cells on both sides', async () => {
    const page = await openPage('/expression_to_kmap');
    await solve(page, '\\overline{B}\\overline{D}+ABCD');

    for (const [x, y] of [[1, 1], [4, 1], [1, 4], [4, 4]]) {
        assert.equal(await groupAt(page, '#kmapCanvas', x, y), 'B̅D̅');
    }
    assert.equal(await groupAt(page, '#kmapCanvas', 3, 3), 'ABCD');
    assert.equal(await groupAt(page, '#kmapCanvas', 2, 2), '');
});

test('more than four variables draw no map and raise no error', async () => {
    const page = await openPage('/');
    await solve(page, 'AB+CD+E');

    assert.equal(await page.$eval('#kmapCanvas', canvas => canvas.kmap), null);
    assert.equal((await gates(page, '#minimalView')).length, 10);
    assert.deepEqual(page.errors, []);
});
